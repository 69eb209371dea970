/*
 * Opens and describes the commercial-management database for one company and one year, built on
 * DatabaseWithTables. The constructor sets the caption, the database name and the scheme version,
 * then creates every table object bound to this instance, registers each one in the inherited
 * tables list, and only then calls checkReferences. Once the base class has opened the database
 * and confirmed the scheme, afterOpenDatabase loads the company settings record and the VAT
 * categories into fields exposed through read-only properties. Before a scheme migration the class
 * rejects one very old layout and, when upgrading from below version 33, removes duplicate records
 * table by table. It also tells the base class which tables user reports should offer, which table
 * holds preset criteria, and which table carries subtables.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using System.ComponentModel;

namespace Em
{
    public class EmDatabase : DatabaseWithTables
    {
        /// <summary>
        /// Copied into schemeVersion by every constructor call, so each instance of this class
        /// targets scheme version 81.
        /// </summary>
        static int staticSchemeVersion = 81;

        /// <summary>
        /// Used three times: in the caption, in the database name, and as the key for the lazy
        /// Company lookup.
        /// </summary>
        string companyId;   
        EvriRio.Company company;
        Year year;
        /// <summary>
        /// Created once and never replaced. ReloadVatCategories clears and refills this same
        /// instance, so a reference taken from the VatCategories property shows the current
        /// contents after each reload.
        /// </summary>
        VatCategories vatCategories = new VatCategories();
        /// <summary>
        /// Stays null until afterOpenDatabase finds a correct scheme or ReloadCompanySettings is
        /// called directly.
        /// </summary>
        SettingsRec companySettings;

        public EmDatabase(EmEnvironment environment, string companyId, Year year)
            : base(environment)
        {
            // The caption is built from the company id and the year. Other code may display it to
            // users.
            caption = "Εμπορική Διαχείριση, εταιρία " + companyId + ", έτος " + year;
            this.companyId = companyId;
            this.year = year;
            // The company id, the year and the fixed "em" part go into the name, so each
            // company-year pair gets its own database.
            dbName = new EvriRio.DAL.DatabaseName(companyId, year, "em");
            schemeVersion = StaticSchemeVersion;
            // The tables list must be filled before checkReferences runs. Reversing these two
            // calls would run the check against an empty list.
            initTables();
            checkReferences();
        }


        public static int StaticSchemeVersion { get { return staticSchemeVersion; } }
        /// <summary>
        /// Loaded from the environment's Sysdata root table on first access, then cached. If
        /// LoadCompany returns null, the field stays null and the load runs again on the next
        /// access.
        /// </summary>
        public Company Company { get { if (company == null) { company = environment.RootTables.Sysdata.LoadCompany(companyId); } return company; } }
        public Year Year {  get { return year; } }
        public VatCategories VatCategories { get { return vatCategories; } }
        public SettingsRec CompanySettings { get { return companySettings; } }
        /// <summary>
        /// Casts the inherited environment back to the EmEnvironment type this class's constructor
        /// requires.
        /// </summary>
        public EmEnvironment Environment { get { return (EmEnvironment)environment; } }

        /// <summary>
        /// Each table field is assigned exactly once, in initTables, and the matching public
        /// properties below only read it.
        /// </summary>
        protected SettingsTable settingsTable;
        protected ItemTable itemTable;
        protected ItemCodeTable itemCodeTable;
        protected RecipesTable recipesTable;
        protected RecipeLinesTable recipeLinesTable;
        protected ItemStorageTable itemStorageTable;
        protected ItemLotTable itemLotTable;
        protected ItemSerialNumsTable itemSerialNumsTable;
        protected ItemDimensionsTable itemDimensionsTable;
        protected ItemCustomerTable itemCustomerTable;
        protected ItemVendorTable itemVendorTable;
        protected CustomerTable customerTable;
        protected VendorTable vendorTable;
        protected SaleTable saleTable;
        protected SaleLineTable saleLineTable;
        protected PurchTable purchTable;
        protected PurchLineTable purchLineTable;
        protected IncomeTable incomeTable;
        protected PaymentTable paymentTable;
        protected EcoTransactionsTable ecoTransactionsTable;
        protected ArNoteTable arNoteTable;        
        protected CommentTable commentTable;
        protected ArtablTable artablTable;
        protected DiakinisiTable diakinisiTable;
        protected DiakinisiLineTable diakinisiLineTable;
        protected ParagogiTable paragogiTable;
        protected ParagogiLineTable paragogiLineTable;
        protected AxiogrTable axiogrTable;
        protected AxiogrPaymentTable axiogrPaymentTable;
        protected AccountsTable accountsTable;
        protected AxiogrTxnsTable axiogrTxnsTable;
        protected AxiogrLineTable axiogrLineTable;
        protected WarrantiesTable warrantiesTable;
        protected InstallationsTable installationsTable;
        protected InstallationItemsTable installationItemsTable;
        protected WorkNotesTable workNotesTable;
        protected WorkNoteItemsTable workNoteItemsTable;
        protected CashRegTotalsTable cashRegTotalsTable;
        protected ImportBridge.ImportBridgeTable importBridgeTable;
        protected OLAP.FactsTable olapFacts;
        protected OLAP.DimensionsTable olapDimensions;
        protected CorrectionsTable correctionsTable;
        protected CorrectionLinesTable correctionLinesTable;
        

        /// <summary>
        /// These fields come after the main group but are created and registered in initTables the
        /// same way as the fields above.
        /// </summary>
        protected SalePayoffsTable salePayoffs;
        protected PurchPayoffsTable purchPayoffs;
        protected PresetCriteriaTable presetCriteria;
        protected RetailRegistersTable retailRegisters;
        protected RetailBatchesTable retailBatches;
        protected RetailSalesTable retailSales;
        protected RetailSaleLinesTable retailSaleLines;


        public SettingsTable Settings { get { return settingsTable; } }        
        public ItemTable Items { get { return itemTable; } }
        public ItemCodeTable ItemCodes { get { return itemCodeTable; } }
        public RecipesTable Recipes { get { return recipesTable; } }
        public RecipeLinesTable RecipeLines { get { return recipeLinesTable; } }
        public ItemStorageTable ItemStorages { get { return itemStorageTable; } }
        public ItemLotTable ItemLots { get { return itemLotTable; } }
        public ItemSerialNumsTable ItemSerialNums { get { return itemSerialNumsTable; } }
        public ItemDimensionsTable ItemDimensions { get { return itemDimensionsTable; } }        
        public ItemCustomerTable ItemCustomers { get { return itemCustomerTable; } }
        public ItemVendorTable ItemVendors { get { return itemVendorTable; } }
        public CustomerTable Customers { get { return customerTable; } }
        public VendorTable Vendors { get { return vendorTable; } }
        public SaleTable Sales { get {return saleTable;} }        
        public SaleLineTable SaleLines { get {return saleLineTable;} }
        public PurchTable Purchases { get {return purchTable;} }
        public PurchLineTable PurchaseLines { get {return purchLineTable;} }
        public IncomeTable Incomes { get { return incomeTable; } }
        public PaymentTable Payments { get { return paymentTable; } }
        public EcoTransactionsTable EcoTxns { get { return ecoTransactionsTable; } }
        public ArNoteTable ArNotes { get { return arNoteTable; } }
        
        public CommentTable Comments { get { return commentTable; } }
        public ArtablTable Artabl { get { return artablTable; } }
        public DiakinisiTable Diakinisi { get { return diakinisiTable; } }
        public DiakinisiLineTable DiakinisiLines { get { return diakinisiLineTable; } }
        public ParagogiTable Paragogi { get { return paragogiTable; } }
        public ParagogiLineTable ParagogiLines { get { return paragogiLineTable; } }
        public AxiogrTable Axiogrs { get { return axiogrTable; } }
        public AxiogrPaymentTable AxiogrPayments { get { return axiogrPaymentTable; } }
        public AccountsTable Accounts { get { return accountsTable; } }
        public AxiogrTxnsTable AxiogrTxns { get { return axiogrTxnsTable; } }
        public AxiogrLineTable AxiogrLines { get { return axiogrLineTable; } }
        public WarrantiesTable Warranties { get { return warrantiesTable; } }
        public InstallationsTable Installations { get { return installationsTable; } }
        public InstallationItemsTable InstallationItems { get { return installationItemsTable; } }
        public WorkNotesTable WorkNotes { get { return workNotesTable; } }
        public WorkNoteItemsTable WorkNoteItems { get { return workNoteItemsTable; } }
        public CashRegTotalsTable CashRegTotals { get { return cashRegTotalsTable; } }
        public ImportBridge.ImportBridgeTable ImportBridge { get { return importBridgeTable; } }
        public OLAP.FactsTable OlapFacts { get { return olapFacts; } }
        public OLAP.DimensionsTable OlapDimensions { get { return olapDimensions; } }
        public CorrectionsTable Corrections { get { return correctionsTable; } }
        public CorrectionLinesTable CorrectionLines { get { return correctionLinesTable; } }

        public SalePayoffsTable SalePayoffs { get { return salePayoffs; } }
        public PurchPayoffsTable PurchPayoffs { get { return purchPayoffs; } }
        public PresetCriteriaTable PresetCriteria { get { return presetCriteria; } }
        public RetailRegistersTable RetailRegisters { get { return retailRegisters; } }
        public RetailBatchesTable RetailBatches { get { return retailBatches; } }
        public RetailSalesTable RetailSales { get { return retailSales; } }
        public RetailSaleLinesTable RetailSaleLines { get { return retailSaleLines; } }


        /// <summary>
        /// Runs every table constructor first and then adds every table to the inherited list. A
        /// new table needs a field, a property, a constructor call here and a tables.Add call. A
        /// table left out of the list is also skipped by the duplicate-key cleanup in
        /// beforeSchemeMigration.
        /// </summary>
        private void initTables()
        {
            settingsTable = new SettingsTable(this);
            itemTable = new ItemTable(this);
            itemCodeTable = new ItemCodeTable(this);
            recipesTable = new RecipesTable(this);
            recipeLinesTable = new RecipeLinesTable(this);
            itemStorageTable = new ItemStorageTable(this);
            itemLotTable = new ItemLotTable(this);
            itemSerialNumsTable = new ItemSerialNumsTable(this);
            itemDimensionsTable = new ItemDimensionsTable(this);
            itemCustomerTable = new ItemCustomerTable(this);
            itemVendorTable = new ItemVendorTable(this);
            customerTable = new CustomerTable(this);
            vendorTable = new VendorTable(this);
            saleTable = new SaleTable(this);
            saleLineTable = new SaleLineTable(this);
            purchTable = new PurchTable(this);
            purchLineTable = new PurchLineTable(this);
            incomeTable = new IncomeTable(this);
            paymentTable = new PaymentTable(this);
            ecoTransactionsTable = new EcoTransactionsTable(this);
            arNoteTable = new ArNoteTable(this);            
            commentTable = new CommentTable(this);
            artablTable = new ArtablTable(this);
            diakinisiTable = new DiakinisiTable(this);
            diakinisiLineTable = new DiakinisiLineTable(this);
            paragogiTable = new ParagogiTable(this);
            paragogiLineTable = new ParagogiLineTable(this);
            axiogrTable = new AxiogrTable(this);
            axiogrPaymentTable = new AxiogrPaymentTable(this);
            accountsTable = new AccountsTable(this);
            axiogrTxnsTable = new AxiogrTxnsTable(this);
            axiogrLineTable = new AxiogrLineTable(this);
            warrantiesTable = new WarrantiesTable(this);
            installationsTable = new InstallationsTable(this);
            installationItemsTable = new InstallationItemsTable(this);
            workNotesTable = new WorkNotesTable(this);
            workNoteItemsTable = new WorkNoteItemsTable(this);
            cashRegTotalsTable = new CashRegTotalsTable(this);
            importBridgeTable = new ImportBridge.ImportBridgeTable(this);
            olapFacts = new OLAP.FactsTable(this);
            olapDimensions = new OLAP.DimensionsTable(this);
            
            correctionsTable = new CorrectionsTable(this);
            correctionLinesTable = new CorrectionLinesTable(this);

            salePayoffs = new SalePayoffsTable(this);
            purchPayoffs = new PurchPayoffsTable(this);            
            presetCriteria = new PresetCriteriaTable(this);
            retailRegisters = new RetailRegistersTable(this);
            retailBatches = new RetailBatchesTable(this);
            retailSales = new RetailSalesTable(this);
            retailSaleLines = new RetailSaleLinesTable(this);

            // beforeSchemeMigration walks the tables in this registration order when it reports
            // progress and deletes duplicates.
            tables.Add(settingsTable);
            tables.Add(itemTable);
            tables.Add(itemCodeTable);
            tables.Add(recipesTable);
            tables.Add(recipeLinesTable);
            tables.Add(itemStorageTable);
            tables.Add(itemLotTable);
            tables.Add(itemSerialNumsTable);
            tables.Add(itemDimensionsTable);
            tables.Add(itemCustomerTable);
            tables.Add(itemVendorTable);
            tables.Add(customerTable);
            tables.Add(vendorTable);
            tables.Add(saleTable);
            tables.Add(saleLineTable);
            tables.Add(purchTable);
            tables.Add(purchLineTable);
            tables.Add(incomeTable);
            tables.Add(paymentTable);
            tables.Add(ecoTransactionsTable);
            tables.Add(arNoteTable);            
            tables.Add(commentTable);
            tables.Add(artablTable);
            tables.Add(diakinisiTable);
            tables.Add(diakinisiLineTable);
            tables.Add(paragogiTable);
            tables.Add(paragogiLineTable);
            tables.Add(axiogrTable);
            tables.Add(axiogrPaymentTable);
            tables.Add(accountsTable);
            tables.Add(axiogrTxnsTable);
            tables.Add(axiogrLineTable);
            tables.Add(warrantiesTable);
            tables.Add(installationsTable);
            tables.Add(installationItemsTable);
            tables.Add(workNotesTable);
            tables.Add(workNoteItemsTable);
            tables.Add(cashRegTotalsTable);
            tables.Add(importBridgeTable);
            tables.Add(olapFacts);
            tables.Add(olapDimensions);
            tables.Add(correctionsTable);
            tables.Add(correctionLinesTable);
            tables.Add(salePayoffs);
            tables.Add(purchPayoffs);
            tables.Add(presetCriteria);
            tables.Add(retailRegisters);
            tables.Add(retailBatches);
            tables.Add(retailSales);
            tables.Add(retailSaleLines);
        }


        /// <summary>
        /// The base implementation runs first. If the scheme it finds is not correct, which is
        /// possible when allowDifferentVersion lets a mismatched database open, settings and VAT
        /// categories are not loaded and keep their previous values (null and empty on the first
        /// open).
        /// </summary>
        protected override void afterOpenDatabase(bool allowDifferentVersion)
        {
            base.afterOpenDatabase(allowDifferentVersion);
            if (!IsCorrectScheme)
                return;
            // Settings load before VAT categories. Neither call depends on the other within this
            // class.
            ReloadCompanySettings();
            ReloadVatCategories();
        }

        /// <summary>
        /// Returns a new list on every call, so callers may change it without affecting this
        /// instance. The list is a fixed subset in a fixed order: for example, settings, lots,
        /// serial numbers and the retail tables are not offered.
        /// </summary>
        public override List<Table> GetUserReportsProposedTables()
        {
            List<Table> l = new List<Table>();
            l.Add(Items);
            l.Add(Customers);
            l.Add(Vendors);
            l.Add(Axiogrs);
            l.Add(Accounts);
            l.Add(ItemStorages);
            l.Add(ItemCodes);
            l.Add(Warranties);
            l.Add(Installations);
            l.Add(InstallationItems);
            l.Add(Recipes);
            l.Add(RecipeLines);
            l.Add(Sales);
            l.Add(SaleLines);
            l.Add(Purchases);
            l.Add(PurchaseLines);
            l.Add(Diakinisi);
            l.Add(DiakinisiLines);
            l.Add(Paragogi);
            l.Add(ParagogiLines);
            l.Add(Corrections);
            l.Add(CorrectionLines);
            l.Add(WorkNotes);
            l.Add(WorkNoteItems);
            l.Add(Incomes);
            l.Add(Payments);
            l.Add(AxiogrTxns);
            l.Add(EcoTxns);
            l.Add(AxiogrLines);
            l.Add(AxiogrPayments);
            l.Add(Artabl);
            return l;
        }
        /// <summary>
        /// Hands the base class the table it uses for saved report criteria.
        /// </summary>
        public override Table GetUserReportsPresetCriteriaTable() {
            return PresetCriteria;
        }
        /// <summary>
        /// Artabl is the one table given to the base class as carrying subtables.
        /// ReloadVatCategories also reads its rows for the VAT categories.
        /// </summary>
        public override TableWithSubtables GetTableWithSubtables() {
            return artablTable;
        }

  

        /// <summary>
        /// The base hook runs first, then the checks specific to this database. The worker is
        /// dereferenced when the existing version is below 33, so it must not be null in that case.
        /// </summary>
        protected override void beforeSchemeMigration(int existingVersion, int targetVersion, BackgroundWorker worker, int progressPercent)
        {
            base.beforeSchemeMigration(existingVersion, targetVersion, worker, progressPercent);
            // A database holding both itmast and ittran aborts the migration with an exception
            // before any change is made here.
            if (Driver.TableExists("itmast") && Driver.TableExists("ittran"))
                throw new Exception("Πολύ παλαιά έκδοση, απαιτείται τεχνικός για τον διαχωρισμό Διακίνησης και Παραγωγής");
            // The cleanup runs only when upgrading from a version below 33. It covers every
            // registered table that has IdFieldNames and already exists physically. Tables without
            // key fields, or not yet created, are skipped. Each table reports progress with the
            // same percentage and its caption.
            if (existingVersion < 33)
            {
                foreach (Table table in tables)
                {
                    worker.ReportProgress(progressPercent, "Ελεγχος διπλών κλειδιών: " + table.Caption);
                    if (table.IdFieldNames != null)
                    {
                        if (Driver.TableExists(table.Name))
                            Driver.DeleteDuplicateRecords(table.Name, table.IdFieldNames);
                    }
                }
            };
        }        

        /// <summary>
        /// Rebuilds the VAT category map from Artabl rows whose PIN_CODE is 'FPA'. Each row becomes
        /// a VatCategory with the normalized code, the description, and PA_PAR01 converted to
        /// decimal.
        /// </summary>
        public void ReloadVatCategories()
        {            
            List<ArtablRec> tabVatList = new List<ArtablRec>();
            // Rows are loaded into a local list first, so the map is cleared only after the query
            // call has returned.
            Artabl.LoadMany("PIN_CODE = 'FPA'", "PA_CODE", "PIN_CODE, PA_CODE, PA_DESCR, PA_PAR01", tabVatList, 0);
            vatCategories.Clear();
            foreach (var vatRec in tabVatList)
            {
                string index = vatRec.PaCode;
                // A code longer than one character that starts with '0' is cut to its second
                // character only. For example, "05" becomes "5" and "012" becomes "1", while "10",
                // "5" and "0" stay as they are. An empty code skips this check and is used as the
                // key "".
                if (index.Length > 1 && index[0] == '0')
                    index = index.Substring(1, 1);
                // Writing through the indexer means two codes that normalize to the same key
                // overwrite each other. For example, "05" and "5" both map to "5", and the row
                // processed later wins.
                vatCategories[index] = new VatCategory(index, vatRec.PaDescr, Cv.ToDecimal(vatRec.PaPar01));
            }
        }
        /// <summary>
        /// Replaces the cached settings record with the stored one, or with a newly created record
        /// if LoadOrCreate finds none. Call it again after settings change so CompanySettings shows
        /// them.
        /// </summary>
        public void ReloadCompanySettings()
        {
            this.companySettings = this.Settings.LoadOrCreate();
        }
    }
}
