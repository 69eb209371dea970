/*
 * Stores alternative codes for items in table arinvc, one row per item and code pair. ItemCodeRec
 * exposes the four columns. ItemCodeTable defines the schema and offers two helpers that read or
 * remove all alternative codes of one item.
 */
using System;
using System.Windows.Forms;
using EvriRio;


namespace Em
{
    public class ItemCodeRec : Record
    {
        public ItemCodeRec(Table table)
            : base(table)
        {
			this.Clear();
		}

		// ==================================================================================================
		//  Attributes
		// ==================================================================================================
	    public string Item
		{ get { return strField("ITEM"); } set { setField("ITEM", value); } }

	    public string Code
		{ get { return strField("CODE"); } set { setField("CODE", value); } }

	    public string Descrip
		{ get { return strField("DESCRIP"); } set { setField("DESCRIP", value); } }

		/// <summary>
		/// Stored as "1" for true and an empty string for false; any non-empty stored value reads
		/// as true.
		/// </summary>
		public bool Flag
		{ get { return strField("F").Length > 0; } set { setField("F", value ? "1" : String.Empty); } }
		// ==================================================================================================
		//  End: Attributes
		// ==================================================================================================
    }
	
	// ==================================================================================================
	// Table: arinvc
	// ==================================================================================================
	public class ItemCodeTable: Table
	{
		public ItemCodeTable(DatabaseWithTables database) : base(database)
		{
			// Attributes
			name = "arinvc";
			caption = "Εναλλακτικοί κωδικοί";

			// Relations
			relations.Add(new Relation("arinvt", "item", "Είδος", "",  "ITEM"));

			// Foreign references
			foreignReferences.Add(new ForeignReference(this, typeof(ItemRec), "ITEM", true, true, null));

			// Fields
			fields.Add("ITEM", "Κωδικός είδους", FieldType.String, 32);
			fields.Add("CODE", "Εναλλακτικός κωδικός", FieldType.String, 32);
			fields.Add("DESCRIP", "Περιγραφή", FieldType.String, 250);
			fields.Add("F", "Εφ", FieldType.String, 1);
			
			// Indexes
			indexes.Add("pk", new string[] { "ITEM", "CODE" }, true );
			indexes.Add("k1", "CODE", false);

			// Lookup columns
			lookupColumns.Add(new QuarofenGridColumn("CODE", "Εναλλακτικός", 18, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("ITEM", "Είδος", 18, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("DESCRIP", "Περιγραφή", 35, -1, HorizontalAlignment.Left, null));

			// Lookup order
			lookupOrder = "CODE";
		}

		public override object Create()
		{
			return new ItemCodeRec(this);
		}

		public ModelList LoadRecordsOfItem(string item)
		{
			// An empty item code returns an empty list without querying.
			if (item.Length == 0)
				return new ModelList();
			
			// The item value goes through the driver's string formatting before it is joined into
			// the condition text.
			string condition = "ITEM = " + this.Database.Driver.FormatString(item);

			return LoadMany(condition);
		}

		public void DeleteRecordsOfItem(string item)
		{
			// An empty item code deletes nothing.
			if (item.Length == 0)
				return;

			string condition = "ITEM = " + this.Database.Driver.FormatString(item);
			// Issues a single DELETE through the driver rather than loading and deleting records
			// one by one.
			string ddl = "DELETE FROM `" + this.Name + "` WHERE " + condition;

			this.Database.Driver.ExecuteNonQuery(ddl);
		}
	}
}
