/*
 * Declares the "workNoteItems" table: its columns, a relation to the item table, and foreign
 * references to the item, warehouse, work-note type and three item-dimension tables. A four-part
 * unique key identifies each line, and non-unique indexes on ITEM and INVDTE support lookups.
 * Lookup grids list seven columns, newest date first. Create produces WorkNoteItemRec instances,
 * and LoadRec and RecExists build the full key from its four parts.
 */
using System;
using EvriRio;
using System.Windows.Forms;
using Em.Artabl.Records;

namespace Em
{
  public class WorkNoteItemsTable : Table 
  {
    public WorkNoteItemsTable(DatabaseWithTables database)
      : base(database)
    {
      name = "workNoteItems";
      caption = "Ανταλλακτικά εργασιών";
      relations.Add(new Relation("arinvt", "itm", "Είδος", "", "ITEM"));

      foreignReferences.Add(new ForeignReference(this, typeof(ItemRec), "ITEM", true, true));

      foreignReferences.Add(new ForeignReference(this, typeof(Em.Artabl.Records.WarehouseArtablRec), "APXVROS", false, true));
      foreignReferences.Add(new ForeignReference(this, typeof(Em.Artabl.Records.WorkNoteTypeArtablRec), "INVCODE", false, true));
      foreignReferences.Add(new ForeignReference(this, typeof(Em.Artabl.Records.ItemDimensionColorArtablRec), "DIM_COLOR", false, true));
      foreignReferences.Add(new ForeignReference(this, typeof(Em.Artabl.Records.ItemDimensionSizeArtablRec), "DIM_SIZE", false, true));
      foreignReferences.Add(new ForeignReference(this, typeof(Em.Artabl.Records.ItemDimension3dArtablRec), "DIM_3D", false, true));
      


      fields.Add("INVCODE", "Παρ/κό", FieldType.String, 4);
      fields.Add("SEIRA", "Σειρά", FieldType.Numeric, 2);
      fields.Add("INVNO", "Αριθμός", FieldType.Numeric, 8);
      fields.Add("LINENO", "Αρ.γραμμής", FieldType.Numeric, 3);
      fields.Add("INVDTE", "Ημ/νία", FieldType.Date, 10);
      fields.Add("ITEM", "Κωδ.Είδους", FieldType.String, 32);
      fields.Add("DESCRIP", "Περιγραφή", FieldType.String, 250);
      fields.Add("TAXCODE", "ΦΠΑ", FieldType.String, 1);
      // PRICE and EXTPRICE both keep 4 decimals, and Recalculate rounds its result to that scale.
      fields.Add("PRICE", "", FieldType.Numeric, 15, 4);
      fields.Add("QTY", "Ποσότητα", FieldType.Numeric, 15, 3);
      // QTY1 has the same 15, 3 size as QTY, so a converted quantity can be compared with the full
      // quantity without loss.
      fields.Add("QTY1", "Μετασχηματισμένη ποσότητα", FieldType.Numeric, 15, 3);
      fields.Add("DISC", "Εκπτωση", FieldType.Numeric, 11, 8);
      fields.Add("EXTPRICE", "", FieldType.Numeric, 15, 4);
      fields.Add("FPITEM", "", FieldType.Numeric, 13, 4);
      fields.Add("REFERENCE", "Αναφορά", FieldType.String, 100);
      fields.Add("APXVROS", "Αποθηκευτικός χώρος", FieldType.String, 4);

      fields.Add("CATEGORY", "Κατηγορία είδους", FieldType.String, 4);
      fields.Add("LOT_ID", "Αρ. Παρτίδας", FieldType.String, 32);
      fields.Add("SERIALNUMS_LIST", "Σειριακοί αριθμοί (με κόμμα)", FieldType.String, 4096);

      fields.Add("DIM_COLOR", "Χρώμα", FieldType.String, 4);
      fields.Add("DIM_SIZE", "Μέγεθος", FieldType.String, 4);
      fields.Add("DIM_3D", "Διαστ.3", FieldType.String, 4);

      fields.Add("NOTES", "Σχόλια γραμμής", FieldType.String, 4096);

      

      // The key is document code, series, number and line number. Because the index is unique, two
      // lines of the same document cannot share a LINENO.
      indexes.Add("pk", new string[] { "INVCODE", "SEIRA", "INVNO", "LINENO" }, true);
      indexes.Add("k1", "ITEM", false);
      indexes.Add("k2", "INVDTE", false);

      lookupColumns.Add(new QuarofenGridColumn("INVCODE", "Παρ", 4, -1, HorizontalAlignment.Left));
      lookupColumns.Add(new QuarofenGridColumn("INVNO", "Α/Α", 8, -1, HorizontalAlignment.Right));
      lookupColumns.Add(new QuarofenGridColumn("ITEM", "Είδος", 18, -1, HorizontalAlignment.Left));
      lookupColumns.Add(new QuarofenGridColumn("INVDTE", "Ημ/νία", 10, -1, HorizontalAlignment.Left));
      lookupColumns.Add(new QuarofenGridColumn("QTY", "Ποσότ.", 12, -1, HorizontalAlignment.Right));
      lookupColumns.Add(new QuarofenGridColumn("PRICE", "Τιμή", 12, -1, HorizontalAlignment.Right));
      lookupColumns.Add(new QuarofenGridColumn("EXTPRICE", "Σύνολο", 12, -1, HorizontalAlignment.Right));
      
      // Lookup results are sorted by date, newest first.
      lookupOrder = "INVDTE DESC";
    }

    
    /// <summary>
    /// Records built here are WorkNoteItemRec instances, which is what the cast in LoadRec expects.
    /// </summary>
    public override object Create()
    {
      return new WorkNoteItemRec(this);
    }

    /// <summary>
    /// Fills all four key parts and casts the base lookup's result to WorkNoteItemRec.
    /// </summary>
    public WorkNoteItemRec LoadRec(string invCode, int seira, string invNo, int lineNo)
    {
      PrimaryKey pk = new PrimaryKey();
      pk["INVCODE"] = invCode;
      pk["SEIRA"] = seira;
      pk["INVNO"] = invNo;
      pk["LINENO"] = lineNo;
      return (WorkNoteItemRec)LoadRec(pk);
    }

    /// <summary>
    /// Uses the same four-part key as LoadRec, but only checks whether the row exists.
    /// </summary>
    public bool RecExists(string invCode, int seira, string invNo, int lineNo)
    {
      PrimaryKey pk = new PrimaryKey();
      pk["INVCODE"] = invCode;
      pk["SEIRA"] = seira;
      pk["INVNO"] = invNo;
      pk["LINENO"] = lineNo;
      return RecExists(pk);
    }

  }
}
