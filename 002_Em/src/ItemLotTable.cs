/*
 * Defines the lot table for items: its name, its link to the item table, its columns, a unique key
 * on item plus lot id, and the columns shown in lookups. Lots of one item are loaded or deleted by
 * building an ITEM condition through the driver's FormatString, and a single lot is loaded by its
 * two-part key. PopupNewLot shows a dialog bound to a lot record, and its lot and date handlers
 * read the item from the newLotRec field, which is set only while the dialog is open. When the
 * dialog ends with OK, the record is inserted inside a transaction.
 */
using System;
using System.Windows.Forms ;

using EvriRio;

namespace Em
{
  public class ItemLotTable : Table
  {
    public ItemLotTable(DatabaseWithTables database)
      : base(database)
    {
      name = "arilot";
      caption = "Παρτίδες ειδών";

      relations.Add(new Relation("arinvt", "item", "Είδος", "", "ITEM"));
      foreignReferences.Add(new ForeignReference(this, typeof(ItemRec), "ITEM", true, true, null));

      fields.Add("ITEM", "Κωδικός", FieldType.String, 32, 0);
      fields.Add("DESCRIP", "Περιγραφή", FieldType.String, 250, 0);
      fields.Add("LOT_ID", "Κωδικός παρτίδας", FieldType.String, 18, 0);
      fields.Add("CREATION", "Δημιουργία", FieldType.Date, 10, 0);
      fields.Add("EXPIRATION", "Λήξη", FieldType.Date, 10, 0);
      fields.Add("REFERENCE", "Αιτιολογία", FieldType.String, 40, 0);

      fields.Add("CLIANAJ", "Αξ.λιαν πωλ.", FieldType.Numeric, 15, 3);
      fields.Add("CLIANQTY", "Ποσ.λιαν.πωλ", FieldType.Numeric, 15, 3);
      fields.Add("CXONDRAJ", "Αξ.χονδρ.πωλ", FieldType.Numeric, 15, 3);
      fields.Add("CXONDRQTY", "Ποσ.χονδρ.πωλ", FieldType.Numeric, 15, 3);
      fields.Add("VLIANAJ", "Αξ.λιαν.αγορ.", FieldType.Numeric, 15, 3);
      fields.Add("VLIANQTY", "Ποσ.λιαν.αγορ.", FieldType.Numeric, 15, 3);
      fields.Add("VXONDRAJ", "Αξ.χονδρ.αγορ.", FieldType.Numeric, 15, 3);
      fields.Add("VXONDRQTY", "Ποσ.χονδρ.αγορ.", FieldType.Numeric, 15, 3);
      fields.Add("YTDEISQTY", "Ποσότ. εισαγ. έτους", FieldType.Numeric, 15, 3);
      fields.Add("YTDEISAJ", "Αξία εισαγ. έτους", FieldType.Numeric, 15, 2);
      fields.Add("YTDEXQTY", "Ποσότ. εξαγ. έτους", FieldType.Numeric, 15, 3);
      fields.Add("YTDEXAJ", "Αξία εξαγ. έτους", FieldType.Numeric, 15, 2);
      fields.Add("APAUTOQTY", "Ποσότητες μεταφερμένης απογραφής", FieldType.Numeric, 15, 3);
      fields.Add("APAUTOAJ", "Αξίες μεταφερμένης απογραφής", FieldType.Numeric, 15, 2);
      fields.Add("APEISQTY", "Ποσότ. εισαγ. απογρ.", FieldType.Numeric, 15, 3);
      fields.Add("APEISAJ", "Αξία εισαγ. απογρ.", FieldType.Numeric, 15, 2);
      fields.Add("APEXQTY", "Ποσότ. εξαγ. απογρ.", FieldType.Numeric, 15, 3);
      fields.Add("APEXAJ", "Αξία εξαγ. απογρ.", FieldType.Numeric, 15, 2);
      fields.Add("YPOL_QTY", "Υπόλοιπο ποσότητας", FieldType.Numeric, 15, 3);
      fields.Add("YPOL_MEAN_VALUE", "Μέση αξία υπολοίπου", FieldType.Numeric, 15, 2);

      fields.Add("YPOLQTY", "Υπόλοιπα (ποσ)", FieldType.String, 360, 0);
      fields.Add("YPOLAJ", "Υπόλοιπα (αξ)", FieldType.String, 360, 0);
      fields.Add("ISTQTY", "Ιστορικό (ποσ)", FieldType.String, 360, 0);
      fields.Add("ISTAJ", "Ιστορικό (αξ)", FieldType.String, 360, 0);

      // The unique key is item plus lot id, so one lot id may appear under different items but
      // only once per item; the lot handler checks the same pair before insertion.
      indexes.Add("pk", new string[] { "ITEM", "LOT_ID" }, true);

      lookupColumns.Add(new QuarofenGridColumn("LOT_ID", "Αρ. Παρτίδας", 18));
      lookupColumns.Add(new QuarofenGridColumn("CREATION", "Δημ/γία", 10));
      lookupColumns.Add(new QuarofenGridColumn("EXPIRATION", "Λήξη", 10));
      lookupColumns.Add(new QuarofenGridColumn("YPOL_QTY", "Υπόλοιπο", 10, -1, HorizontalAlignment.Right));
      lookupOrder = "LOT_ID";
    }


    public override object Create()
    {
      return new ItemLotRec(this);
    }

    public ModelList LoadRecordsOfItem(string item)
    {
      // A null or empty item returns an empty list without querying, so no condition with an empty
      // code is ever sent.
      if (item == null || item.Length == 0)
        return new ModelList();

      // The item passes through the driver's FormatString before being concatenated into the
      // condition, and the lots come back ordered by LOT_ID.
      string condition = "ITEM = " + database.Driver.FormatString(item);
      return LoadMany(condition, "LOT_ID");
    }

    public void DeleteRecordsOfItem(string item)
    {
      // An empty code returns without touching the table; otherwise the DELETE runs directly, with
      // no transaction opened here.
      if (item.Length == 0)
        return;

      string condition = "ITEM = " + database.Driver.FormatString(item);
      string cmd1 = "DELETE FROM `" + Name + "` WHERE " + condition;
      Database.Driver.ExecuteNonQuery(cmd1);
    }

    #region new lot popup

    /// <summary>
    /// Holds the record being edited while the popup is open, because the handlers receive only the
    /// typed text and need the item code and table; it is null at all other times.
    /// </summary>
    ItemLotRec newLotRec;

    public bool PopupNewLot(Form ownerForm, string itemCode, string itemDescr, ref ItemLotRec lotRec)
    {
      QuarofenForm sb = new QuarofenForm();
      sb.SetSize(12, 60);

      if (ownerForm != null)
        sb.Text = ownerForm.Text;
      sb.Say(1, 17, "Νέα Παρτίδα");
      sb.Line(2, 1, 50);

      sb.Say(3, 1, "Είδος");
      sb.Say(4, 1, "Περιγραφή");
      sb.Say(5, 1, "Αρ. Παρτίδας");
      sb.Say(5, 35, "(?=επόμενος)");
      sb.Line(6, 1, 50);
      sb.Say(7, 1, "Δημιουργία");
      sb.Say(8, 1, "Λήξη");

      sb.Say(9, 1, "Αιτιολογία");

      sb.Show(3, 14, 18, "ITEM");
      sb.Show(4, 14, 35, "DESCRIP");
      sb.Get(5, 14, 18, "LOT_ID", newLotPopup_lotHandler);
      sb.Get(7, 14, 8, "CREATION", newLotPopup_dateHandler);
      sb.Get(8, 14, 8, "EXPIRATION", newLotPopup_dateHandler);

      sb.Get(9, 14, 40, "REFERENCE");

      // Set before ShowDialog because the handlers run during the dialog; ITEM and DESCRIP are
      // filled in so the display-only fields show them.
      newLotRec = lotRec;
      newLotRec["ITEM"] = itemCode;
      newLotRec["DESCRIP"] = itemDescr;
      sb.Bind(lotRec);

      DialogResult r = sb.ShowDialog(ownerForm);
      // Cleared whatever the dialog result, before any insert is attempted.
      newLotRec = null;

      if (r != DialogResult.OK)
        return false;

      // The insert is wrapped in a transaction: on an exception it is rolled back, the message is
      // shown and false is returned, so true means the lot was stored.
      Database.Driver.BeginTransaction();
      try
      {
        lotRec.Insert();
        Database.Driver.CommitTransaction();
      }
      catch (Exception ex)
      {
        Database.Driver.RollbackTransaction();
        Quest.Inform("Σφάλμα κατά την καταχώρηση:\r\n" + ex.Message, ownerForm);
        return false;
      }
      return true;

    }

    bool newLotPopup_lotHandler(QuarofenTextBox sender, object boundObj, ref string text,
      Form ownerForm)
    {
      // Empty text is rejected.
      if (text.Length == 0)
        return false;

      // When the typed text ends with a question mark, it is passed to the next-code strategy scoped
      // to this item's lots, which may replace it with a generated lot number.
      if (text.EndsWith("?"))
      {
        // The extra condition limits numbering to lots of the same item, so lot ids of other items
        // do not count.
        EvriRio.Strategies.NextCodeStrategy nbs = new EvriRio.Strategies.NextCodeStrategy(
        newLotRec.Table, "LOT_ID", text, "ITEM = " + Database.Driver.FormatString(newLotRec.Item));
        text = nbs.GetNextCode();
      }

      // The check runs after any generated replacement: for example, if lot "L1" already exists
      // for this item, typing "L1" shows the message and returns false.
      if (newLotRec.Table.Count("ITEM = " + Database.Driver.FormatString(newLotRec.Item) +
          " AND LOT_ID = " + Database.Driver.FormatString(text)) > 0)
      {
        Quest.Inform("Ο αριθμός παρτίδας \"" + text + "\" υπάρχει ήδη", ownerForm);
        return false;
      }

      return true;
    }

    bool newLotPopup_dateHandler(QuarofenTextBox sender, object boundObj, ref string text,
      Form ownerForm)
    {
      // The typed date is converted and written back through the ref parameter, so the field holds
      // the reformatted text; this handler never rejects input.
      DateTime dt = Cv.ToDateTime(text);
      text = Cv.ToString(dt);
      return true;
    }

    #endregion

    #region database operations

    public ItemLotRec LoadRec(string itemCode, string lotId)
    {
      // The key is built from both parts of the unique index, and the base lookup's result is cast
      // to ItemLotRec.
      PrimaryKey pk = new PrimaryKey();
      pk["ITEM"] = itemCode;
      pk["LOT_ID"] = lotId;
      return (ItemLotRec)LoadRec(pk);
    }

    #endregion

  }
}
