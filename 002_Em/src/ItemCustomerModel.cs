/*
 * Stores per-customer data for an item, such as the customer's own code and description, price,
 * two discounts and a reference, in the "arinvtCust" table. Each row is keyed by the pair ITEM and
 * CUSTNO. The table class loads or deletes all rows of one item or one customer through two shared
 * helpers that build a single-column filter. Empty or null keys make loads return an empty list
 * and deletes do nothing.
 */
using System;
using EvriRio;

namespace Em
{
    public class ItemCustomerRec : Record
    {
        public ItemCustomerRec(Table table) : base(table)
        {
            this.Clear();
        }

        public string Item
        {
            get { return this.strField("ITEM"); }
            set { this.setField("ITEM", value); }
        }

        public string Descrip
        {
            get { return this.strField("DESCRIP"); }
            set { this.setField("DESCRIP", value); }
        }
		
		public string CustNo
		{
            get { return this.strField("CUSTNO"); }
            set { this.setField("CUSTNO", value); }
		}
		
		public string Company
		{
            get { return this.strField("COMPANY"); }
            set { this.setField("COMPANY", value); }
		}
		
		public string SpecCode
        {
            get { return this.strField("SPEC_CODE"); }
            set { this.setField("SPEC_CODE", value); }
        }

        public string SpecDescrip
        {
            get { return this.strField("SPEC_DESCRIP"); }
            set { this.setField("SPEC_DESCRIP", value); }
        }
		
        public decimal Price
        {
            get { return decField("PRICE"); }
            set { this.setField("PRICE", value); }
        }
        
        public decimal Disc
        {
            get { return decField("DISC"); }
            set { this.setField("DISC", value); }
        }

        public decimal Disc2
        {
            get { return decField("DISC2"); }
            set { this.setField("DISC2", value); }
        }
		
		public string Reference
		{
			get { return this.strField("REFERENCE"); }
			set { this.setField("REFERENCE", value); }
		}
    }

    public class ItemCustomerTable : Table
    {
        public ItemCustomerTable(DatabaseWithTables database) : base(database)
        {
            this.name = "arinvtCust";
            this.caption = "Είδη ανά πελάτη";
            
            relations.Add(new Relation("arinvt", "item", "Είδος", "", "ITEM"));
            relations.Add(new Relation("arcust", "cust", "Πελάτης", "", "CUSTNO"));
            
            // Both ITEM and CUSTNO refer to existing item and customer records.
            foreignReferences.Add(new ForeignReference(this, typeof(ItemRec), "ITEM", true, true, null));
            foreignReferences.Add(new ForeignReference(this, typeof(CustomerRec), "CUSTNO", true, true, null));

			this.fields.Add("ITEM",      "Είδος",   FieldType.String, 32, 0);
			this.fields.Add("DESCRIP",   "Περιγραφή", FieldType.String, 250, 0);
			this.fields.Add("CUSTNO",    "Πελάτης", FieldType.String, 20, 0);
			this.fields.Add("COMPANY",   "Επωνυμία", FieldType.String, 100, 0);
            this.fields.Add("SPEC_CODE", "Κωδ. είδους πελάτη", FieldType.String, 32, 0);
            this.fields.Add("SPEC_DESCRIP","Περιγραφή πελάτη",  FieldType.String, 250, 0);
            this.fields.Add("PRICE",     "Τιμή μονάδος",   FieldType.Numeric, 15, 4);
            this.fields.Add("DISC",      "Εκπτ",   FieldType.Numeric, 5, 2);
            this.fields.Add("DISC2",     "Εκπτ 2", FieldType.Numeric, 5, 2);
			this.fields.Add("REFERENCE", "Αιτιολογία", FieldType.String, 100, 0);

            // The composite unique key allows one row per item/customer pair, and LoadRec fills
            // both of its parts.
            indexes.Add("pk", new string[] { "ITEM", "CUSTNO" }, true);

            lookupColumns.Add(new QuarofenGridColumn("CUSTNO", "Κωδικός", 18, -1, System.Windows.Forms.HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("COMPANY", "Περιγραφή", 35, -1, System.Windows.Forms.HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("PRICE", "Τιμή", 15, -1, System.Windows.Forms.HorizontalAlignment.Right, null));
            lookupColumns.Add(new QuarofenGridColumn("DISC", "Εκπτ", 18, -1, System.Windows.Forms.HorizontalAlignment.Left, null));
			
            lookupOrder = "COMPANY";
        }

        public override object Create()
        {
            return new ItemCustomerRec(this);
        }
		
		/// <summary>
		/// Επιστρέφει ένα record για το συγκεκριμένο itemCode και custNo
		/// ή null αν δε βρέθηκε κάτι
		/// </summary>
		public Record LoadRec (string itemCode, string custNo)
		{
			// Both key parts are set. The result is returned as a plain Record, so callers cast it
			// to ItemCustomerRec themselves.
			PrimaryKey key = new PrimaryKey ();
			key["ITEM"] = itemCode;
			key["CUSTNO"] = custNo;

            return base.LoadRec(key);
        }

        public ModelList LoadRecordsOfItem (string item)
		{
			// The item and customer variants differ only in the column name passed to the shared
			// helper.
			return loadManyRecords("ITEM", item);
		}

		public ModelList LoadRecordsOfCustomer(string custno)
		{
			return loadManyRecords("CUSTNO", custno);
		}
		
		public void DeleteRecordsOfItem (string item)
		{
			deleteManyRecords("ITEM", item);
		}
		
		public void DeleteRecordsOfCustomer(string custno)
		{
			deleteManyRecords("CUSTNO", custno);
		}
		
		protected ModelList loadManyRecords (string field, string value)
		{
			// A null or empty value returns an empty list without querying, so callers can iterate
			// the result without a null check.
			if(value == null || value.Length == 0)
				return new ModelList();

            // Results are ordered by the customer's own item code.
            return base.LoadMany (field + " = " + this.database.Driver.FormatString(value), "SPEC_CODE");
		}
		
		public void deleteManyRecords (string field, string value)
		{
			// A null or empty value returns without executing any SQL, so no rows with an empty
			// key are removed.
			if(value == null || value.Length == 0)
				return;

            // The value is formatted by the driver's FormatString, while the column name is
            // inserted into the SQL exactly as passed.
            string sql = "DELETE FROM `" + this.Name + "` WHERE " + field + " = " + this.database.Driver.FormatString(value);
			database.Driver.ExecuteNonQuery(sql);
		}
    }
}
