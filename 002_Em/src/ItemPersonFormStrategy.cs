/*
 * Supplies what an ItemPersonForm needs for one of four price-list views linking items with
 * customers or vendors. The base class holds the database, builders for the item, customer, vendor
 * and shared columns, and lookup validators that fill both code and name on a row; its virtual
 * hooks return empty defaults. Each subclass loads one owning record in its constructor and builds
 * its columns from the helpers. It loads the matching rows into a model under "records" and, on
 * save, deletes all stored rows of that owner before inserting the grid rows with the owner's
 * fields stamped on.
 */
using System;
using System.Windows.Forms;
using EvriRio;

namespace Em
{
    class ItemPersonFormStrategy
    {
        /// <summary>
        /// Used by all validators and subclasses for lookups, loads and saves.
        /// </summary>
        protected EmDatabase database;

        public ItemPersonFormStrategy(EmDatabase database)
        {
            this.database = database;
        }

        public virtual string GetFormCaption()
        {
            return string.Empty;
        }

        /// <summary>
        /// The subclasses override this directly; the base returns the empty collection from
        /// getSpecificColumns.
        /// </summary>
        public virtual QuarofenGridColumnCollection GetColumns()
        {
            return this.getSpecificColumns();
        }

        /// <summary>
        /// Code column, then name column. Both validators write ITEM and DESCRIP, so picking
        /// through either column fills the pair.
        /// </summary>
        protected virtual void addItemColumns(QuarofenGridColumnCollection columns)
        {
            columns.Add(new QuarofenGridColumn(
                    "ITEM",
                    "Είδος",
                    18,
                    validateItem));
            columns.Add(new QuarofenGridColumn(
                    "DESCRIP",
                    "Περιγραφή",
                    20,
                    validateItemDescr));
        }

        /// <summary>
        /// Customer pair: both columns look up the Customers table and set CUSTNO and COMPANY
        /// together.
        /// </summary>
        protected virtual void addCustomerColumns(QuarofenGridColumnCollection columns)
        {
            columns.Add(new QuarofenGridColumn(
                    "CUSTNO",
                    "Πελάτης",
                    10,
                    validateCustNo));
            columns.Add(new QuarofenGridColumn(
                    "COMPANY",
                    "Επωνυμία",
                    20,
                    validateCustComp));
        }

        /// <summary>
        /// Vendor pair. It shares the COMPANY key with the customer pair, but each subclass adds
        /// only one of the two.
        /// </summary>
        protected virtual void addVendorColumns(QuarofenGridColumnCollection columns)
        {
            columns.Add(new QuarofenGridColumn(
                    "VENDNO",
                    "Προμηθευτής",
                    10,
                    validateVendNo));
            columns.Add(new QuarofenGridColumn(
                    "COMPANY",
                    "Επωνυμία",
                    20,
                    validateVendComp));
        }

        /// <summary>
        /// Columns that every view shows after its entity columns.
        /// </summary>
        protected virtual void addCommonColumns(QuarofenGridColumnCollection columns)
        {
            // The price column takes its digits setting from CompanySettings.PriceDecimalDigits.
            columns.Add(new QuarofenGridColumn(
                    "PRICE",
                    "Τιμή",
                    12,
                    this.database.CompanySettings.PriceDecimalDigits,
                    HorizontalAlignment.Right,
                    null));
            columns.Add(new QuarofenGridColumn(
                    "DISC",
                    "Εκπτ%",
                    6,
                    2,
                    HorizontalAlignment.Right,
                    null));

            // DISC2 is added only while the ShowDisc2Columns flag is on, so the index of every
            // column after it shifts by one with that flag.
            if (this.database.Environment.Flags.IsOn(EmFlags.ShowDisc2Columns))
            {
                columns.Add(new QuarofenGridColumn(
                        "DISC2",
                        "Εκπτ2%",
                        6,
                        2,
                        HorizontalAlignment.Right,
                        null));
            }

            // SPEC_CODE is free text, checked by validateCode only for being non-empty.
            columns.Add(new QuarofenGridColumn(
                    "SPEC_CODE",
                    "Εναλ. Κωδικός",
                    18,
                    validateCode));

            // REFERENCE passes null as its validator.
            columns.Add(new QuarofenGridColumn(
                    "REFERENCE",
                    "Αιτιολογία",
                    20,
                    -1,
                    HorizontalAlignment.Left,
                    null));
        }

        protected virtual QuarofenGridColumnCollection getSpecificColumns()
        {
            return new QuarofenGridColumnCollection();
        }

        /// <summary>
        /// Default rows are plain ModelBase objects. Each subclass returns its table instead, so
        /// new grid rows have the record type its SaveModel casts to.
        /// </summary>
        public virtual IObjectFactory GetModelFactory()
        {
            return ModelBase.DefaultFactory;
        }

        //---------------------------------------------------------------------
        // Validators.
        //

        protected bool validateCustNo(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // The validators share one pattern: search the table by the column's field, reject
            // when nothing is chosen (null key), load the record, write both code and name to the
            // row, and replace the typed text with this column's value. Example: typing part of a
            // customer number and picking a match sets CUSTNO and COMPANY and leaves the full
            // number in the cell.
            IModel model = boundObj as IModel;

            PrimaryKey result = SearchStrategy.SearchingFor(
                table: this.database.Customers,
                fieldName: "CUSTNO",
                enteredText: text,
                ownerForm: ownerForm);

            if (result == null)
            {
                return false;
            }

            CustomerRec rec = (CustomerRec)this.database.Customers.LoadRec(result);

            model["CUSTNO"] = rec.CustNo;
            model["COMPANY"] = rec.Company;
            text = rec.CustNo;
            return true;
        }

        protected bool validateCustComp(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            IModel model = boundObj as IModel;

            PrimaryKey result = SearchStrategy.SearchingFor(
                table: this.database.Customers,
                fieldName: "COMPANY",
                enteredText: text,
                ownerForm: ownerForm);

            if (result == null)
            {
                return false;
            }

            CustomerRec rec = (CustomerRec)this.database.Customers.LoadRec(result);

            model["CUSTNO"] = rec.CustNo;
            model["COMPANY"] = rec.Company;
            // The text becomes the company name, since this validator serves the name column.
            text = rec.Company;
            return true;
        }

        protected bool validateVendNo(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            IModel model = boundObj as IModel;

            // Same flow against Vendors, filling VENDNO and COMPANY.
            PrimaryKey result = SearchStrategy.SearchingFor(
                table: this.database.Vendors,
                fieldName: "VENDNO",
                enteredText: text,
                ownerForm: ownerForm);

            if (result == null)
            {
                return false;
            }

            VendorRec rec = (VendorRec)this.database.Vendors.LoadRec(result);

            model["VENDNO"] = rec.VendNo;
            model["COMPANY"] = rec.Company;
            text = rec.VendNo;
            return true;
        }

        protected bool validateVendComp(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            IModel model = boundObj as IModel;

            PrimaryKey result = SearchStrategy.SearchingFor(
                table: this.database.Vendors,
                fieldName: "COMPANY",
                enteredText: text,
                ownerForm: ownerForm);

            if (result == null)
            {
                return false;
            }

            VendorRec rec = (VendorRec)this.database.Vendors.LoadRec(result);

            model["VENDNO"] = rec.VendNo;
            model["COMPANY"] = rec.Company;
            text = rec.Company;
            return true;
        }

        protected bool validateItem(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            IModel model = boundObj as IModel;

            // Item lookups fill ITEM and DESCRIP the same way.
            PrimaryKey result = SearchStrategy.SearchingFor(
                table: this.database.Items,
                fieldName: "ITEM",
                enteredText: text,
                ownerForm: ownerForm);

            if (result == null)
            {
                return false;
            }

            ItemRec rec = (ItemRec)this.database.Items.LoadRec(result);

            model["ITEM"] = rec.Item;
            model["DESCRIP"] = rec.Descrip;
            text = rec.Item;
            return true;
        }

        protected bool validateItemDescr(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            IModel model = boundObj as IModel;

            PrimaryKey result = SearchStrategy.SearchingFor(
                table: this.database.Items,
                fieldName: "DESCRIP",
                enteredText: text,
                ownerForm: ownerForm);

            if (result == null)
            {
                return false;
            }

            ItemRec rec = (ItemRec)this.database.Items.LoadRec(result);

            model["ITEM"] = rec.Item;
            model["DESCRIP"] = rec.Descrip;
            text = rec.Descrip;
            return true;
        }

        /// <summary>
        /// Empty text is rejected; any non-empty text is kept as typed.
        /// </summary>
        protected bool validateCode(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // This is a free of choice column.
            //
            return (text.Length > 0);
        }

        /// <summary>
        /// Accepts anything, including empty text.
        /// </summary>
        protected bool validateDescr(QuarofenTextBox sender, object boundObj, ref string text, Form ownerForm)
        {
            // Free of choice column.
            //
            return true;
        }

        //---------------------------------------------------------------------

        public virtual void GetEntityCaptions(ref string code_caption, ref string description_caption)
        {
        }

        /// <summary>
        /// The base model has no "records" entry. Subclasses put their loaded rows under that key,
        /// which the form's grid is bound to.
        /// </summary>
        public virtual object LoadModel()
        {
            return new ModelBase();
        }

        /// <summary>
        /// The base saves nothing.
        /// </summary>
        public virtual void SaveModel(object model)
        {
        }
    }

    /// <summary>
    /// Customers priced for one item; the rows come from ItemCustomers, filtered by the item code.
    /// </summary>
    class ItemCustomersStrategy : ItemPersonFormStrategy
    {
        ItemRec itemRec;

        public ItemCustomersStrategy(EmDatabase database, string itemCode)
            : base(database)
        {
            // The item is loaded once, and its code and description are reused for the caption,
            // the query and every saved row.
            this.itemRec = database.Items.LoadRec(itemCode);
        }

        //---------------------------------------------------------------------

        public override string GetFormCaption()
        {
            return "Τιμοκατάλογος είδους - " + this.itemRec.Descrip;
        }

        public override QuarofenGridColumnCollection GetColumns()
        {
            QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
            this.addCustomerColumns(columns);
            this.addCommonColumns(columns);
            return columns;
        }

        public override IObjectFactory GetModelFactory()
        {
            return this.database.ItemCustomers;
        }

        //---------------------------------------------------------------------

        public override void GetEntityCaptions(ref string code_caption, ref string description_caption)
        {
            // The captions name the owning entity, the item, not the customers shown in the grid.
            code_caption = "Είδος";
            description_caption = "Περιγραφή";
        }

        //---------------------------------------------------------------------

        public override object LoadModel()
        {
            ModelBase model = new ModelBase();
            // The item code is passed through Driver.FormatString before it goes into the filter;
            // rows come back ordered by CUSTNO.
            model["records"] = database.ItemCustomers.LoadMany("ITEM = " + database.Driver.FormatString(this.itemRec.Item), "CUSTNO");
            return model;
        }

        public override void SaveModel(object model)
        {
            // Save replaces everything: every stored row of the item is removed, then each grid
            // row is stamped with the item's code and description and inserted, so a row deleted
            // in the grid is gone from the table. The cast to ItemCustomerRec depends on every row
            // coming from ItemCustomers, through LoadMany or the factory.
            this.database.ItemCustomers.DeleteRecordsOfItem(this.itemRec.Item);
            foreach (ItemCustomerRec rec in ((ModelBase)model).RelatedModelList("records"))
            {
                rec.Item = this.itemRec.Item;
                rec.Descrip = this.itemRec.Descrip;
                rec.Insert();
            }
        }
    }

    /// <summary>
    /// Vendor counterpart of ItemCustomersStrategy, working on ItemVendors and ordering by VENDNO.
    /// </summary>
    class ItemVendorsStrategy : ItemPersonFormStrategy
    {
        ItemRec itemRec;

        public ItemVendorsStrategy(EmDatabase database, string itemCode)
        : base(database)
        {
            this.itemRec = database.Items.LoadRec(itemCode);
        }

        //---------------------------------------------------------------------

        public override string GetFormCaption()
        {
            return "Τιμοκατάλογος αγοράς - " + this.itemRec.Descrip;
        }

        public override QuarofenGridColumnCollection GetColumns()
        {
            QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
            this.addVendorColumns(columns);
            this.addCommonColumns(columns);
            return columns;
        }

        public override IObjectFactory GetModelFactory()
        {
            return this.database.ItemVendors;
        }

        //---------------------------------------------------------------------

        public override object LoadModel()
        {
            ModelBase model = new ModelBase();
            model["records"] = database.ItemVendors.LoadMany("ITEM = " + database.Driver.FormatString(this.itemRec.Item), "VENDNO");
            return model;
        }

        public override void GetEntityCaptions(ref string code_caption, ref string description_caption)
        {
            code_caption = "Είδος";
            description_caption = "Περιγραφή";
        }

        public override void SaveModel(object model)
        {
            // The same replace-all save keyed on the item, against ItemVendors.
            this.database.ItemVendors.DeleteRecordsOfItem(this.itemRec.Item);
            foreach (ItemVendorRec rec in ((ModelBase)model).RelatedModelList("records"))
            {
                rec.Item = this.itemRec.Item;
                rec.Descrip = this.itemRec.Descrip;
                rec.Insert();
            }
        }
    }

    /// <summary>
    /// Items priced for one customer. It shares the ItemCustomers table with ItemCustomersStrategy
    /// but filters and replaces by CUSTNO, and orders by ITEM.
    /// </summary>
    class CustomerItemsStrategy : ItemPersonFormStrategy
    {
        CustomerRec custRec;

        public CustomerItemsStrategy(EmDatabase database, string customerCode)
            : base(database)
        {
            this.custRec = database.Customers.LoadRec(customerCode);
        }

        //---------------------------------------------------------------------

        public override string GetFormCaption()
        {
            return "Τιμοκατάλογος πελάτη - " + this.custRec.Company;
        }

        public override QuarofenGridColumnCollection GetColumns()
        {
            QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
            this.addItemColumns(columns);
            this.addCommonColumns(columns);
            return columns;
        }

        public override IObjectFactory GetModelFactory()
        {
            return this.database.ItemCustomers;
        }

        //---------------------------------------------------------------------

        public override void GetEntityCaptions(ref string code_caption, ref string description_caption)
        {
            code_caption = "Πελάτης";
            description_caption = "Επωνυμία";
        }

        //---------------------------------------------------------------------

        public override object LoadModel()
        {
            ModelBase model = new ModelBase();
            model["records"] = database.ItemCustomers.LoadMany("CUSTNO = " + database.Driver.FormatString(this.custRec.CustNo), "ITEM");
            return model;
        }

        public override void SaveModel(object model)
        {
            // Deletes only this customer's rows, then stamps each grid row with its CustNo and
            // Company before inserting it.
            this.database.ItemCustomers.DeleteRecordsOfCustomer(this.custRec.CustNo);
            foreach (ItemCustomerRec rec in ((ModelBase)model).RelatedModelList("records"))
            {
                rec.CustNo = this.custRec.CustNo;
                rec.Company = this.custRec.Company;
                rec.Insert();
            }
        }
    }

    /// <summary>
    /// Items priced for one vendor, on ItemVendors keyed by VENDNO.
    /// </summary>
    class VendorItemsStrategy : ItemPersonFormStrategy
    {
        VendorRec vendRec;

        public VendorItemsStrategy(EmDatabase database, string vendorCode)
            : base(database)
        {
            this.vendRec = database.Vendors.LoadRec(vendorCode);
        }

        //---------------------------------------------------------------------

        public override string GetFormCaption()
        {
            return "Τιμοκατάλογος προμηθευτή - " + this.vendRec.Company;
        }

        public override QuarofenGridColumnCollection GetColumns()
        {
            QuarofenGridColumnCollection columns = new QuarofenGridColumnCollection();
            this.addItemColumns(columns);
            this.addCommonColumns(columns);
            return columns;
        }

        public override IObjectFactory GetModelFactory()
        {
            return this.database.ItemVendors;
        }

        //---------------------------------------------------------------------

        public override void GetEntityCaptions(ref string code_caption, ref string description_caption)
        {
            code_caption = "Προμ/τής";
            description_caption = "Επωνυμία";
        }

        //---------------------------------------------------------------------

        public override object LoadModel()
        {
            ModelBase model = new ModelBase();
            model["records"] = database.ItemVendors.LoadMany("VENDNO = " + database.Driver.FormatString(this.vendRec.VendNo), "ITEM");
            return model;
        }

        public override void SaveModel(object model)
        {
            // Replace-all save limited to this vendor's rows; each row gets the vendor's code and
            // company before it is inserted.
            this.database.ItemVendors.DeleteRecordsOfVendor(this.vendRec.VendNo);
            foreach (ItemVendorRec rec in ((ModelBase)model).RelatedModelList("records"))
            {
                rec.VendNo = this.vendRec.VendNo;
                rec.Company = this.vendRec.Company;
                rec.Insert();
            }
        }
    }
}
