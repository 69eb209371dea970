/*
 * Stores links between items and vendors in the "arinvtVend" table, keyed by the pair of ITEM and
 * VENDNO. Each link carries the vendor's own code, description, price and two discounts.
 * ItemVendorTable declares the columns and the relations to "arinvt" and "apvend", and its helpers
 * load or delete every row of one item or one vendor. Those helpers build their WHERE text with
 * the driver's FormatString and do nothing for a null or empty value.
 */
using EvriRio;
using System.Windows.Forms;

namespace Em
{
    /// <summary>
    /// One item-vendor row, with typed access to its columns.
    /// </summary>
    public class ItemVendorRec : EvriRio.Record
    {
        public ItemVendorRec(Table table)
            : base(table)
        {
            this.Clear();
        }

        public string Item { get { return base.strField("ITEM"); } set { base.setField("ITEM", value); } }
        public string Descrip { get { return base.strField("DESCRIP"); } set { base.setField("DESCRIP", value); } }
        public string VendNo { get { return base.strField("VENDNO"); } set { base.setField("VENDNO", value); } }
        public string Company { get { return base.strField("COMPANY"); } set { base.setField("COMPANY", value); } }
        public string SpecCode { get { return base.strField("SPEC_CODE"); } set { base.setField("SPEC_CODE", value); } }
        public string SpecDescrip { get { return base.strField("SPEC_DESCRIP"); } set { base.setField("SPEC_DESCRIP", value); } }
        /// <summary>
        /// PRICE has 4 decimals, while DISC and DISC2 are 5 wide with 2 decimals.
        /// </summary>
        public decimal Price { get { return base.decField("PRICE"); } set { base.setField("PRICE", value); } }
        public decimal Disc { get { return base.decField("DISC"); } set { base.setField("DISC", value); } }
        public decimal Disc2 { get { return base.decField("DISC2"); } set { base.setField("DISC2", value); } }
        public string Reference { get { return base.strField("REFERENCE"); } set { base.setField("REFERENCE", value); } }
    }

    public class ItemVendorTable : EvriRio.Table
    {
        public ItemVendorTable(EvriRio.DatabaseWithTables database)
            : base(database)
        {
            // The table name is also placed, in back quotes, into the DELETE built by
            // deleteManyRecords.
            this.name = "arinvtVend";
            this.caption = "Είδη ανά προμηθευτή";

            this.relations.Add(new Relation("arinvt", "item", "Είδος", "", "ITEM"));
            this.relations.Add(new Relation("apvend", "vend", "Προμηθευτής", "", "VENDNO"));

            // Foreign references to VendorRec through VENDNO and to ItemRec through ITEM, each
            // with two true flags.
            this.foreignReferences.Add(new ForeignReference(this, typeof(VendorRec), "VENDNO", true, true, null));
            this.foreignReferences.Add(new ForeignReference(this, typeof(ItemRec), "ITEM", true, true, null));

            this.fields.Add("ITEM", "Είδος", FieldType.String, 32);
            this.fields.Add("DESCRIP", "Περιγραφή", FieldType.String, 250);
            this.fields.Add("VENDNO", "Προμηθευτής", FieldType.String, 20);
            this.fields.Add("COMPANY", "Επωνυμία", FieldType.String, 100);
            this.fields.Add("SPEC_CODE", "Κωδ. είδους προμηθευτή", FieldType.String, 32);
            this.fields.Add("SPEC_DESCRIP", "Περιγραφή προμηθευτή", FieldType.String, 250);
            this.fields.Add("PRICE", "Τιμή μονάδος", FieldType.Numeric, 15, 4);
            this.fields.Add("DISC", "Εκπτ", FieldType.Numeric, 5, 2);
            this.fields.Add("DISC2", "Εκπτ 2", FieldType.Numeric, 5, 2);
            this.fields.Add("REFERENCE", "Αιτιολογία", FieldType.String, 100);
            
            // The unique key is made of two columns, so one item may appear once for each vendor.
            this.indexes.Add("pk", new string[] { "ITEM", "VENDNO" }, true);

            this.lookupColumns.Add(new QuarofenGridColumn("VEND_CODE", "Κωδικός", 18, -1, HorizontalAlignment.Left, null));
            this.lookupColumns.Add(new QuarofenGridColumn("VEND_DESCRIP", "Περιγραφή", 35, -1, HorizontalAlignment.Left, null));
            this.lookupColumns.Add(new QuarofenGridColumn("PRICE", "Τιμή", 15, -1, HorizontalAlignment.Right, null));
            this.lookupColumns.Add(new QuarofenGridColumn("DISC", "Εκπτ", 18, -1, HorizontalAlignment.Left, null));

            // COMPANY sets the lookup order, and loadManyRecords uses it to sort.
            this.lookupOrder = "COMPANY";
        }

        public override object Create()
        {
            return new ItemVendorRec(this);
        }

        /// <summary>
        /// Looks up a row by both key columns. It returns the base Record type, so callers must
        /// cast to ItemVendorRec themselves.
        /// </summary>
        public EvriRio.Record LoadRec(string itemCode, string vendNo)
        {
            return this.LoadRec(new PrimaryKey() {
                { "ITEM", itemCode },
                { "VENDNO", vendNo }
            });
        }

        /// <summary>
        /// Returns all vendor rows for one item, or an empty list when item is null or empty.
        /// </summary>
        public ModelList LoadRecordsOfItem(string item)
        {
            return this.loadManyRecords("ITEM", item);
        }

        public ModelList LoadRecordsOfVendor(string vendno)
        {
            return this.loadManyRecords("VENDNO", vendno);
        }

        /// <summary>
        /// Removes every row for one item and does nothing for a null or empty code.
        /// </summary>
        public void DeleteRecordsOfItem(string item)
        {
            this.deleteManyRecords("ITEM", item);
        }

        public void DeleteRecordsOfVendor(string vendno)
        {
            this.deleteManyRecords("VENDNO", vendno);
        }

        /// <summary>
        /// A null or empty value returns a new empty list and runs no query. Otherwise, for
        /// example, field "ITEM" with value "A1" gives "ITEM = " followed by "A1" as formatted by
        /// the driver.
        /// </summary>
        protected ModelList loadManyRecords(string field, string value)
        {
            if (value == null || value.Length == 0)
                return new ModelList();

            string where = field + " = " + database.Driver.FormatString(value);
            // The rows are ordered by the table's lookup order.
            return this.LoadMany(where, this.lookupOrder);
        }

        /// <summary>
        /// Runs a raw DELETE straight through the driver, so no record objects are loaded and no
        /// per-record hooks run. A null or empty value deletes nothing.
        /// </summary>
        public void deleteManyRecords(string field, string value)
        {
            if (value == null || value.Length == 0)
                return;

            string sql = "DELETE FROM `" + this.Name + "` WHERE " + field + " = " + database.Driver.FormatString(value);
            this.Database.Driver.ExecuteNonQuery(sql);
        }
    }
}
