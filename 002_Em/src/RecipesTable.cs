/*
 * Defines the recipe header table "cook", its links to items and customers, and two migrations.
 * When a migration crosses version 61, the step before the structure change splits the old single
 * table arcook into cook headers and cook_lines rows, then drops arcook. When it crosses version
 * 46, the step after the structure change updates every recipe for KB_NEUTRAL_SEARCH, which
 * RecipeRec computes in its before-insert and before-update hooks from COOKNO, ITEM and DESCRIP.
 * DeleteRecordsOfItem removes recipes by their produced item with one SQL delete.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;

namespace Em
{
	/// <summary>
	/// Πίνακας εγγραφών των συντάγματων
	/// </summary>
	public class RecipesTable : Table
	{
		public RecipesTable(DatabaseWithTables database) : base (database)
		{
			this.name = "cook";
			this.caption = "Συνταγές ειδών";

			this.relations.Add(new Relation("arinvt", "item", "Είδος (σύνθετο)", "", "ITEM"));
			this.relations.Add(new Relation("arcust", "cust", "Πελάτης", "", "CUSTNO"));

			this.foreignReferences.Add(new ForeignReference(this, typeof(ItemRec), "ITEM", false, true));
			this.foreignReferences.Add(new ForeignReference(this, typeof(Em.CustomerRec), "CUSTNO", false, true));

			this.fields.Add("COOKNO", "Κωδ.Συνταγής", FieldType.String, 32);
			this.fields.Add("DESCRIP", "Περιγραφή", FieldType.String, 250);
			this.fields.Add("KB_NEUTRAL_SEARCH", "Keyboard neutral δεδομένα αναζήτησης", FieldType.String, 250);
			this.fields.Add("CUSTNO", "Πελάτης", FieldType.String, 20);
			this.fields.Add("ITEM", "Κωδικός είδους", FieldType.String, 32);
			this.fields.Add("QTY", "Παραγόμενη ποσότητα", FieldType.Numeric, 15, 6);
			this.fields.Add("PHASE", "Φάση", FieldType.String, 4);
			this.fields.Add("WASTAGE_PERCENT", "Φύρα %", FieldType.Numeric, 7, 3);
			this.fields.Add("REFERENCE", "Αιτιολογία", FieldType.String, 100);
			this.fields.Add("NOTES", "Σημειώσεις", FieldType.String, 65536);

			Strategies.CustomFieldsStrategy.AddCustomFieldsToTable(this, 4, 2, 2);

			// COOKNO alone is the unique key, matching LoadRec(string) and the CookNo that lines
			// inherit.
			this.indexes.Add("pk", new string[] { "COOKNO" }, true);
			this.indexes.Add("k1", "ITEM", false);

			//Βοηθητικό
			this.captionFieldNames = new string[] { "COOKNO", "DESCRIP" };

			//Παραμετροι για Lookup
			this.lookupColumns.Add(new QuarofenGridColumn("COOKNO", "Κωδικός", 18, -1, HorizontalAlignment.Left));
			this.lookupColumns.Add(new QuarofenGridColumn("DESCRIP", "Περιγραφή", 35, -1, HorizontalAlignment.Left));
			this.lookupColumns.Add(new QuarofenGridColumn("ITEM", "Είδος", 18, -1, HorizontalAlignment.Left));
			this.lookupColumns.Add(new QuarofenGridColumn("CUSTNO", "Πελάτης", 10, -1, HorizontalAlignment.Left));
			this.lookupOrder = "COOKNO";
			this.lookupFilter = "";
		}

		public override object Create() { return new RecipeRec(this); }

		/// <summary>Φορτώνει και επιστρέφει ένα RecipeRec.</summary>
		public RecipeRec LoadRec(string cookNo)
		{ return (RecipeRec)this.LoadRec(new PrimaryKey("COOKNO", cookNo)); }

		public void DeleteRecordsOfItem(string item)
		{
			// An empty item returns without touching the database, so rows with a blank ITEM are
			// never deleted through here. A null item throws on Length.
			if (item.Length == 0)
				return;
			
			// The value is formatted by the driver and the table name is backtick-quoted. Every
			// recipe whose ITEM matches is removed in a single statement.
			string filter = "ITEM = " + this.database.Driver.FormatString(item);
			string strSql = "DELETE FROM `" + this.Name + "` WHERE " + filter;    
	        this.Database.Driver.ExecuteNonQuery(strSql);
		}
		
		protected override void onBeforeStructureMigration(int existingVersion, int targetVersion)
		{
			// Runs when moving from 60 or below to 61 or above. Going from 60 to 61 splits the
			// table; going from 61 to 62 does not.
			if (existingVersion <= 60 && targetVersion >= 61) this.breakTableToMasterDetail();
		}
		
		protected override void onAfterStructureMigration(int existingVersion, int targetVersion)
		{
			if (existingVersion < 46 && targetVersion >= 46)
				this.migrateKbNeutralSearch();
		}
		
		private void migrateKbNeutralSearch()
		{
			foreach (PrimaryKey pk in this.LoadIdentities())
				this.LoadRec(pk).Update("KB_NEUTRAL_SEARCH");
		}
		
		private void breakTableToMasterDetail()
		{
			// Proceeds only when neither cook nor cook_lines exists yet and arcook does. A second
			// run, or a database without the old table, therefore does nothing.
			if (this.Database.Driver.TableExists("cook") || database.Driver.TableExists("cook_lines") || !this.Database.Driver.TableExists("arcook"))
				return;
			
			RecipeLinesTable lines = new RecipeLinesTable(database);
			// Both new tables are created before any rows are written.
			this.database.Driver.CreateTable(this.GetStructure());
			this.database.Driver.CreateTable(lines.GetStructure());

			// migrate
			List<ModelBase> masters = new List<ModelBase>();
			// Rows with FLAG '1' supply the ITEM values that become recipe headers.
			this.database.Driver.ExecuteQuery("SELECT `ITEM` FROM arcook WHERE `FLAG` = '1'", ModelBase.DefaultFactory, masters);
			
			foreach (ModelBase master in masters)
			{
				List<ModelBase> recs = new List<ModelBase>();
				// For each header, every arcook row with that ITEM is fetched whatever its FLAG,
				// and all of those rows become lines.
				this.database.Driver.ExecuteQuery("SELECT * FROM arcook WHERE `ITEM` = " + this.database.Driver.FormatString(Cv.ToString(master["ITEM"])), ModelBase.DefaultFactory, recs);
				
				if (recs.Count == 0)
					continue;
				
				// The header takes CookNo and Item from the old ITEM, and description, search text
				// and notes from the first row. Qty is set to 1, and the remaining fields are
				// blank or zero.
				RecipeRec masterRec = (RecipeRec)this.Create();
				masterRec.CookNo = Cv.ToString(recs[0]["ITEM"]);
				masterRec.Descrip = Cv.ToString(recs[0]["DESCRIP"]);
				masterRec.KeyboardNeutralSearch = Cv.ToString(recs[0]["KB_NEUTRAL_SEARCH"]);
				masterRec.CustNo = string.Empty;
				masterRec.Item = Cv.ToString(recs[0]["ITEM"]);
				masterRec.Qty = Decimal.One;
				masterRec.WastagePercent = Decimal.Zero;
				masterRec.Phase = string.Empty;
				masterRec.Reference = string.Empty;
				masterRec.Notes = Cv.ToString(recs[0]["NOTES"]);
				masterRec.Insert();
				
				int lineNo = 1;
				foreach (ModelBase line in recs)
				{
					RecipeLineRec lineRec = (RecipeLineRec)lines.Create();
					lineRec.CookNo = masterRec.CookNo;
					lineRec.LineNo = lineNo++;
					lineRec.Item = Cv.ToString(line["SUBITEM"]);
					lineRec.Descr = Cv.ToString(line["SUBDESCR"]);
					lineRec.Qty = Cv.ToDecimal(line["SUBQTY"]);
					lineRec.WastagePercent = Decimal.Zero;
					lineRec.Steady = Cv.ToString(line["SUBSTDY"]);
					lineRec.Phase = string.Empty;
					lineRec.Processing = string.Empty;
					lineRec.Reference = string.Empty;
					lineRec.Insert();
				}
			}
			
			// arcook is dropped only after every header and its lines have been inserted. An
			// exception earlier leaves the old table in place.
			this.database.Driver.DropTable("arcook");
		}
	}
}
