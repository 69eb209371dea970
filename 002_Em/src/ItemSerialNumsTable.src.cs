/*
 * Defines the table of item serial numbers and their per-serial quantity and value totals, keyed
 * by item and serial. Besides schema and lookup setup, it offers per-item load and delete helpers
 * and renames the older table during migration. It also runs a modal dialog for entering a new
 * serial. That dialog stores the record being edited in a field so the serial-number validation
 * handler can read its item while the form is open.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Strategies;

namespace Em
{
    public class ItemSerialNumsTable : Table
    {
        /// <summary>
        /// Set only while PopupNewSerialNum's dialog is shown, and cleared right after it closes.
        /// The SN handler depends on it being non-null.
        /// </summary>
        private ItemSerialNumRec newSerialNumRec;

        public ItemSerialNumsTable(DatabaseWithTables database) : base(database)
        {
            name = "arinvtSerialNums";
            caption = "Σειριακοί αριθμοί ειδών";

            relations.Add(new Relation("arinvt", "item", "Είδος", "", "ITEM"));

            foreignReferences.Add(new ForeignReference(this, typeof(ItemRec), "ITEM", true /* allow links */, true /* cascade changes */));

            fields.Add("ITEM", "Κωδικός", FieldType.String, 32);
            fields.Add("DESCRIP", "Περιγραφή", FieldType.String, 250);
            fields.Add("SN", "Serial Number", FieldType.String, 30);
			fields.Add("REFERENCE", "Αιτιολογία", FieldType.String, 100);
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

            // The unique key is ITEM plus SN, so the same serial number may exist under different
            // items.
            indexes.Add("pk", new string[] { "ITEM", "SN" }, true);

			lookupColumns.Add(new QuarofenGridColumn("SN", "Serial Number", 18));
			lookupColumns.Add(new QuarofenGridColumn("ITEM", "Κωδικός", 18));
			lookupColumns.Add(new QuarofenGridColumn("DESCRIP", "Περιγραφή", 35));
			lookupColumns.Add(new QuarofenGridColumn("YPOL_QTY", "Υπόλοιπο", 10, 0, HorizontalAlignment.Right));

			lookupOrder = "SN";
        }

        public override object Create()
        {
            return new ItemSerialNumRec(this);
        }

		/// <summary>
		/// An empty or null item code returns an empty list instead of querying. Otherwise rows
		/// come back sorted by SN.
		/// </summary>
		public ModelList LoadRecordsOfItem(String item)
		{
			if (item == null || item.Length == 0)
			{
				return new ModelList();
			}
			String filter = "ITEM = " + database.Driver.FormatString(item);
			return LoadMany(filter, "SN");
		}

        /// <summary>
        /// The empty-item check matters here. Without it, the DELETE would run with an empty ITEM
        /// filter value.
        /// </summary>
        public void DeleteRecordsOfItem(String item)
        {
            if (item == null || item.Length == 0)
            {
                return;
            }
            String filter = "ITEM = " + database.Driver.FormatString(item);
            // The table name is wrapped in backticks and the item value goes through FormatString.
            String sql = "DELETE FROM `" + this.Name + "` WHERE " + filter;
            this.Database.Driver.ExecuteNonQuery(sql);
        }

        protected override void onBeforeStructureMigration(int existingVersion, int targetVersion)
        {
            // Ο πίνακας έχει πλέον το όνομα "arinvtSerialNums" αντί για "itemSerialNums"
            if (database.Driver.TableExists("itemSerialNums") && !database.Driver.TableExists(this.name))
            {
                // Runs only when the old table exists and the new name does not, so a later
                // migration never renames twice or overwrites existing data.
                this.Database.Driver.RenameTable("itemSerialNums", this.GetStructure());
            }
        }

		/// <summary>
		/// Fills ITEM and DESCRIP on the passed record, shows it in a modal form, and inserts it
		/// only on OK. A cancelled dialog returns false without saving. An insert failure is rolled
		/// back, reported to the user and also returns false.
		/// </summary>
		public Boolean PopupNewSerialNum(System.Windows.Forms.Form ownerForm, String itemCode, String itemDescr, ref ItemSerialNumRec serialNumRec)
		{
			QuarofenForm myForm = new QuarofenForm();
			myForm.SetSize(12, 60);
			if (ownerForm != null)
			{
				myForm.Text = ownerForm.Text;
			}

			myForm.Say(1, 17, "Νέος Σειριακός Αριθμός");
			myForm.Line(2, 1, 50);
			myForm.Say(3, 1, "Είδος");
			myForm.Say(4, 1, "Περιγραφή");
			myForm.Say(5, 1, "Σειρ. Αριθμός");
			myForm.Say(5, 35, "(?=επόμενος)");
			myForm.Line(6, 1, 50);
			myForm.Say(7, 1, "Αιτιολογία");

			myForm.Show(3, 14, 18, "ITEM");
			myForm.Show(4, 14, 35, "DESCRIP");
			myForm.Get(5, 14, 18, "SN", newSerialNumPopup_snHandler);
			myForm.Get(7, 14, 40, "REFERENCE");

			// The field is set before ShowDialog because the SN handler bound at the Get call
			// reads the item from it.
			this.newSerialNumRec = serialNumRec;
			newSerialNumRec["ITEM"] = itemCode;
			newSerialNumRec["DESCRIP"] = itemDescr;
			myForm.Bind(serialNumRec);

			DialogResult result = myForm.ShowDialog(ownerForm);
			// Cleared right after the dialog closes, whatever the result, so no stale record
			// outlives the popup.
			this.newSerialNumRec = null;
			if (result != DialogResult.OK)
			{
				return false;
			}

			// The insert runs in its own transaction, so a failed insert leaves nothing
			// half-written.
			this.database.Driver.BeginTransaction();
			try
			{
				serialNumRec.Insert();
				this.database.Driver.CommitTransaction();
			}
			catch (Exception ex)
			{
				this.database.Driver.RollbackTransaction();
				Quest.Inform("Σφάλμα κατά την καταχώρηση:\r\n" + ex.Message, ownerForm);
				return false;
			}
			return true;
		}

        /// <summary>
        /// Validates the SN text box. Empty text is rejected. The text may be rewritten through the
        /// ref parameter, and the result is accepted only if this item has no row with that serial.
        /// </summary>
        private Boolean newSerialNumPopup_snHandler(QuarofenTextBox sender, Object boundObj, ref String text, Form ownerForm)
        {
            if (text.Length == 0)
            {
                return false;
            }
            // Input ending with a question mark goes through NextCodeStrategy, limited to this
            // item's serials, which replaces the text with a generated next code.
            if (text.EndsWith("?"))
            {
                NextCodeStrategy ncs = new NextCodeStrategy(newSerialNumRec.Table, "SN", text, "ITEM = " + database.Driver.FormatString(newSerialNumRec.Item));
                text = ncs.GetNextCode();
            }
            // The duplicate check uses the text after any '?' replacement, so a generated code is
            // checked too.
            if (newSerialNumRec.Table.Count("ITEM = " + database.Driver.FormatString(newSerialNumRec.Item) + " AND SN = " + database.Driver.FormatString(text)) > 0)
            {
                Quest.Inform("Ο σειριακός αριθμός \"" + text + "\" υπάρχει ήδη", ownerForm);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the ITEM plus SN key that matches the table's primary key.
        /// </summary>
        public ItemSerialNumRec LoadRec(String itemCode, String serialNum)
        {
            PrimaryKey pk = new PrimaryKey();
            pk["ITEM"] = itemCode;
            pk["SN"] = serialNum;
            return (ItemSerialNumRec)LoadRec(pk);
        }
    }
}
